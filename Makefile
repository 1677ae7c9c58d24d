src/bin/Program.dll: src/_Default.aspx.cs
	mkdir -p src/bin
	mcs -t:library -r:System.Web -r:System.Data -r:System.Configuration -out:$@ $<

run: src/bin/Program.dll
	python3 stubs/sqlserver.py src/App_Data/Shop.sql stubs/shops.sql & \
	fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 & \
	nginx -p $(CURDIR)/ -c nginx.conf -g 'daemon off;'

test:
	bash tests/login.sh
