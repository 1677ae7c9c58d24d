#!/usr/bin/env bash
# Signs in as a browser does, on the site that make run starts.
set -m
make run > /dev/null 2>&1 &
trap "kill -- -$!" EXIT
url=http://127.0.0.1:8080/Default.aspx
jar=$(mktemp)
for i in {1..60}; do curl -sf $url > /dev/null && break; sleep 1; done
passed=0 failed=0

check() {
    if grep -q "$2" <<< "$3"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "failed: $1"; fi
}

login() {
    form=(-d "Login1\$UserName=$1" -d "Login1\$Password=$2" -d 'Login1$LoginButton=Log+In')
    for field in $(curl -s -c $jar $url | grep -o '__[A-Z]*" value="[^"]*' | sed 's/" value="/=/'); do
        form+=(--data-urlencode "$field")
    done
    curl -sL -c $jar -b $jar $url "${form[@]}"
}

check 'north signs in' 'North Street 7' "$(login north n0rth)"
check 'a signed-in shop is sent on' '8080/$' "$(curl -sL -c $jar -b $jar -o /dev/null -w '%{url_effective}' "$url?ReturnUrl=%2f")"
check 'a wrong password is refused' 'Username and/or password is incorrect.' "$(login north wrong)"
check 'east is not activated' 'Account has not been activated.' "$(login east e4st)"
echo "$passed passed, $failed failed"
[ $failed = 0 ]
